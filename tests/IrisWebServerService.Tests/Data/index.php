<?php echo "php-cgi ", PHP_VERSION, " behind nginx port ", $_SERVER["SERVER_PORT"];
